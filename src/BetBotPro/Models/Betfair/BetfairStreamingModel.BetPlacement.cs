/*
 * Turns a list of BetToPlace into exchange orders, either simulated locally or sent through
 * PlaceBets, CancelBets and ReplaceBets. Each bet that gets an id is recorded in
 * BetsNotSettledDict and BetIdToSystem, and the whole list then goes to the staking plan of the
 * first bet's system. Limit stakes below MinBetSize are placed at a larger size at an extreme
 * price, cut back with a partial cancel, then repriced, so the bet that remains has the requested
 * size and price. Only the first bet's market and system are read, so every method needs a
 * non-empty list. PlaceBetsLive links instructions to reports by CustomerOrderRef and rolls back
 * its placed bets when any step fails, while PlaceBetsLiveOld links them by list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using NLog;
using DateTime = System.DateTime;
using Order = Betfair.ESASwagger.Model.Order;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Simulates placement without calling the exchange. Each bet at or above
        /// MinBetSizeOverride gets a generated id, is recorded as unsettled and gets a synthetic
        /// Order in OrdersByBetId, so later code can treat it like a streamed order. Smaller bets
        /// get no id but are still passed to the staking plan.
        /// </summary>
        private void PlaceBetsSim(List<BetToPlace> bets, bool simulatedOrderPlacedInLiveMode)
        {
            int numBetsPlaced = 0;
            for (int i = 0; i < bets.Count; i++)
            {
                if (bets[i].Size >= MinBetSizeOverride)
                {
                    // The pause spaces out the timestamps, whose finest unit is milliseconds, so
                    // that two bets in one call do not get the same id. An id is the system name,
                    // an underscore and a 15-digit UTC timestamp.
                    Thread.Sleep(10);
                    string betId = bets[i].SystemName + "_" + DateTime.UtcNow.ToString("yyMMddHHmmssfff");
                    bets[i].BetId = betId;
                    numBetsPlaced++;

                    // The bet is stored under its new id, overwriting any earlier entry with that
                    // id.
                    BetsNotSettledDict.AddOrUpdate(bets[i].BetId, bets[i], (key, oldValue) => bets[i]);
                    BetIdToSystem.AddOrUpdate(bets[i].BetId, bets[i].SystemName, (key, oldValue) => bets[i].SystemName);

                    Order simOrder = new Order();
                    simOrder.Id = bets[i].BetId;
                    simOrder.MarketId = bets[i].MarketId;
                    simOrder.SelectionId = bets[i].SelectionId;
                    simOrder.P = bets[i].Price;
                    simOrder.S = Math.Round(bets[i].Size, 2);
                    simOrder.Bsp = null;
                    // Side, persistence and order type are cast by their numeric values, so
                    // BetToPlace's enums must share the underlying values of Order's enums.
                    simOrder.Side = (Order.SideEnum)bets[i].Side;
                    simOrder.Status = Order.StatusEnum.Ec;
                    simOrder.Pt = (Order.PtEnum)bets[i].PersistenceType;
                    simOrder.Ot = (Order.OtEnum)bets[i].OrderType;

                    // Pd and Md get the same Unix-millisecond timestamp.
                    DateTimeOffset date = new DateTimeOffset(DateTime.UtcNow);
                    long milliseconds = date.ToUnixTimeMilliseconds();
                    simOrder.Pd = milliseconds;
                    simOrder.Md = milliseconds;
                    // Avp, Sm, Sl, Sc and Sv start at zero, and Sr copies the rounded size S.
                    simOrder.Avp = 0;
                    simOrder.Sm = 0;
                    simOrder.Sr = simOrder.S;
                    simOrder.Sl = 0;
                    simOrder.Sc = 0;
                    simOrder.Sv = 0;
                    simOrder.Rac = "";
                    simOrder.Rc = "Simulator";
                    simOrder.SimulatedOrder = true;
                    simOrder.SimulatedOrderPlacedInLiveMode = simulatedOrderPlacedInLiveMode;
                    OrdersByBetId.AddOrUpdate(simOrder.Id, simOrder, (key, oldValue) => simOrder);
                }
            }

            // ToArray snapshots the settings before the loop. The first entry whose SystemName
            // equals the first bet's system is fetched again by that name, and its staking plan
            // gets the whole list. The loop stops at the first match and does nothing when none
            // matches.
            var betControlSetting = SystemSettingsDict.ToArray().Select(x => x.Value).ToList();
            foreach (ControlSettings cs in betControlSetting)
            {
                if (cs.SystemName == bets.First().SystemName)
                {
                    ControlSettings ce = null;
                    if (SystemSettingsDict.TryGetValue(cs.SystemName, out ce))
                    {
                        ce.StakingPlan.CalcBet(bets);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only bets at or above MinBetSizeOverride with a LIMIT or LIMIT_ON_CLOSE order type
        /// produce instructions, so instruction and bet positions can differ. instructionBetIndex
        /// maps instruction position to bet position, and belowMinIndex lists the instruction
        /// positions of below-minimum stakes.
        /// </summary>
        private void PlaceBetsLiveOld(List<BetToPlace> bets)
        {
            string marketId = bets[0].MarketId;
            IList<PlaceInstruction> instructions = new List<PlaceInstruction>();
            bool placeMinBet = false;
            List<int> belowMinIndex = new List<int>();
            List<int> instructionBetIndex = new List<int>();
            int betPosition = -1;
            int instructionCounter = 0;
            foreach (var bet in bets)
            {
                betPosition++;
                if (bet.Size >= MinBetSizeOverride)
                {
                    if (bet.OrderType == OrderType.LIMIT)
                    {
                        PlaceInstruction instruction = new PlaceInstruction();
                        instruction.SelectionId = bet.SelectionId;
                        instruction.Handicap = 0;
                        instruction.Side = bet.Side;
                        instruction.OrderType = bet.OrderType;

                        LimitOrder limitOrder = new LimitOrder();
                        limitOrder.PersistenceType = bet.PersistenceType;
                        limitOrder.Price = Math.Round(bet.Price, 2);
                        limitOrder.Size = Math.Round(bet.Size, 2);

                        // With MinBetSize 2 and a stake of 0.5, the order goes out as 2.5 at 1000
                        // for a back or 1.01 for a lay. These are the ends of the exchange price
                        // ladder, which keeps the order from matching. Cancelling 2 later leaves
                        // 0.5, which is then repriced.
                        if (limitOrder.Size < MinBetSize)
                        {
                            placeMinBet = true;
                            belowMinIndex.Add(instructionCounter);
                            limitOrder.Size = Math.Round(MinBetSize + limitOrder.Size, 2);
                            if (instruction.Side == Side.BACK)
                            {
                                limitOrder.Price = 1000;
                            }
                            else
                            {
                                limitOrder.Price = 1.01;
                            }
                        }

                        instruction.LimitOrder = limitOrder;

                        // customerRef advances once per instruction, but its value is not put on
                        // the instructions built here.
                        customerRef++;
                        instructionCounter++;
                        instructions.Add(instruction);
                        instructionBetIndex.Add(betPosition);
                    }
                    else if (bet.OrderType == OrderType.LIMIT_ON_CLOSE)
                    {
                        PlaceInstruction instruction = new PlaceInstruction();
                        instruction.SelectionId = bet.SelectionId;
                        instruction.Handicap = 0;
                        instruction.Side = bet.Side;
                        instruction.OrderType = bet.OrderType;

                        LimitOnCloseOrder limitOnCloseOrder = new LimitOnCloseOrder();
                        // The stored liability is sent negated and rounded, so -10.004 becomes 10.
                        limitOnCloseOrder.Liability = Math.Round(-bet.Liability_LIMIT_ON_CLOSE, 2);
                        limitOnCloseOrder.Price = Math.Round(bet.Price, 2);

                        instruction.LimitOnCloseOrder = limitOnCloseOrder;

                        customerRef++;
                        instructionCounter++;
                        instructions.Add(instruction);
                        instructionBetIndex.Add(betPosition);
                    }
                }
            }

            // All instructions go in one call for the first bet's market. A null report ends the
            // method before any bet is recorded or the staking plan runs.
            var pReport = PlaceBets(marketId, instructions);
            ReplaceExecutionReport rReport = null;
            if (pReport == null)
            {
                NLog.Log(LogLevel.Error, "Error: PlaceExecutionReport pReport == null", "Logs");
                foreach (var bet in bets)
                {
                    NLog.Log(LogLevel.Info, "Failed Bet: Side: " + bet.Side + " Price: " + bet.Price + " Size: " + bet.Size, "Logs");
                }
                return;
            }
            else if (pReport.Status != ExecutionReportStatus.SUCCESS)
            {
                // On a non-success report, a BET ERROR event keyed by the current UTC time as text
                // is recorded, built from the first instruction report's error code. The method
                // then falls through to the id mapping below.
                MarketEvents mEvent = new MarketEvents()
                {
                    EventTimeStamp = DateTime.Now,
                    EventName = "BET ERROR",
                    EventType = "BET ERROR",
                    MarketId = pReport.MarketId,
                    SystemName = "",
                    SystemDisplayName = "",
                    EventDetails = pReport.Status.ToString() + " " + pReport.ErrorCode.ToString() + " " + pReport.InstructionReports[0].ErrorCode.ToString(),
                    UniqueId = DateTime.UtcNow.ToString(),
                };

                foreach (var bet in bets)
                {
                    NLog.Log(LogLevel.Info, "Failed Bet: Side: " + bet.Side + " Price: " + bet.Price + " Size: " + bet.Size, "Logs");
                }

                MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);
                NLog.Log(LogLevel.Error, pReport.Status.ToString() + " " + pReport.ErrorCode.ToString() + " " + pReport.InstructionReports[0].ErrorCode.ToString(), "Logs");
            }
            else if (placeMinBet && pReport.Status == ExecutionReportStatus.SUCCESS)
            {
                // Exactly MinBetSize is cancelled from each padded bet, found in the place report
                // by instruction position, which leaves the requested stake.
                IList<CancelInstruction> cancelInstructions = new List<CancelInstruction>();
                foreach (var index in belowMinIndex)
                {
                    CancelInstruction cancelInstruction = new CancelInstruction();
                    cancelInstruction.BetId = pReport.InstructionReports[index].BetId;
                    cancelInstruction.SizeReduction = Math.Round(MinBetSize, 2);
                    cancelInstructions.Add(cancelInstruction);
                }

                customerRef++;
                var cancelExecutionReport = CancelBets(marketId, cancelInstructions);

                // Each padded bet is repriced to its bet's requested price. Replace instructions
                // follow belowMinIndex order, so replace report entry k belongs to
                // belowMinIndex[k].
                IList<ReplaceInstruction> replaceInstructions = new List<ReplaceInstruction>();
                foreach (var index in belowMinIndex)
                {
                    ReplaceInstruction replaceInstruction = new ReplaceInstruction();
                    replaceInstruction.BetId = pReport.InstructionReports[index].BetId;
                    // belowMinIndex holds instruction positions. They index the place report, and
                    // instructionBetIndex maps them to bets.
                    replaceInstruction.NewPrice = Math.Round(bets[instructionBetIndex[index]].Price, 2);
                    replaceInstructions.Add(replaceInstruction);
                }

                customerRef++;
                rReport = ReplaceBets(marketId, replaceInstructions);

                // A bet whose cancel removed at least the requested reduction is recorded in
                // belowMinCancelledBets under its originally placed id.
                if (cancelExecutionReport.InstructionReports != null && cancelExecutionReport.InstructionReports.Count > 0)
                {
                    foreach (var ins in cancelExecutionReport.InstructionReports)
                    {
                        var betId = ins.Instruction.BetId;
                        var requestedAmount = ins.Instruction.SizeReduction.Value;
                        if (ins.SizeCancelled >= requestedAmount)
                        {
                            belowMinCancelledBets.AddOrUpdate(betId, betId, (key, oldValue) => betId);
                        }
                    }
                }
            }

            // instrIndex is the bet's instruction position, or -1 when no instruction was made. A
            // padded bet takes the id of the bet created by its replace, found at its position k
            // in belowMinIndex. Other bets take the place report id at their instruction position.
            int index2 = 0;
            for (int i = 0; i < bets.Count; i++)
            {
                var instrIndex = instructionBetIndex.IndexOf(i);
                if (belowMinIndex.Contains(instrIndex))
                {
                    var k = belowMinIndex.IndexOf(instrIndex);
                    if (rReport != null && rReport.InstructionReports.Count > k)
                    {
                        bets[i].BetId = rReport.InstructionReports[k].PlaceInstructionReport.BetId;
                        index2++;
                    }
                }
                else if (instrIndex >= 0)
                {
                    // Report entries are read by the instruction position of the bet; skipped
                    // bets have no entry.
                    bets[i].BetId = pReport.InstructionReports[instrIndex].BetId;
                }

                // Only bets that ended up with an id are tracked as unsettled.
                if (bets[i].BetId != null)
                {
                    index2++;
                    BetsNotSettledDict.AddOrUpdate(bets[i].BetId, bets[i], (key, oldValue) => bets[i]);
                    BetIdToSystem.AddOrUpdate(bets[i].BetId, bets[i].SystemName, (key, oldValue) => bets[i].SystemName);
                }
            }

            // The staking plan of the first bet's system gets the whole list, as in the simulated
            // path.
            var betControlSetting = SystemSettingsDict.ToArray().Select(x => x.Value).ToList();
            foreach (ControlSettings cs in betControlSetting)
            {
                if (cs.SystemName == bets.First().SystemName)
                {
                    ControlSettings ce = null;
                    if (SystemSettingsDict.TryGetValue(cs.SystemName, out ce))
                    {
                        ce.StakingPlan.CalcBet(bets);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Counter behind CustomerOrderRef. It persists across calls on this instance, so each call
        /// continues the sequence.
        /// </summary>
        private int _uniqueBetId { get; set; }
        /// <summary>
        /// Places every bet in the list, with no MinBetSizeOverride filter, and matches reports to
        /// bets by CustomerOrderRef. betsPlaced tracks the ids of live bets. If the place, cancel
        /// or replace step fails, those bets are cancelled and nothing is recorded or staked.
        /// </summary>
        private void PlaceBetsLive(List<BetToPlace> placeBetList)
        {
            IList<PlaceInstruction> instructions = new List<PlaceInstruction>();
            string marketId = placeBetList[0].MarketId;
            bool placeMinBet = false;
            bool cancelBets = false;
            Dictionary<string, string> betIdForInstruction = new Dictionary<string, string>();
            Dictionary<string, PlaceInstruction> betBelowMinDict = new Dictionary<string, PlaceInstruction>();
            Dictionary<string, DateTime> betPlacedDateDict = new Dictionary<string, DateTime>();
            Dictionary<string, string> betsPlaced = new Dictionary<string, string>();
            List<string> belowMinBetIndex = new List<string>();
            for (int i = 0; i < placeBetList.Count; i++)
            {
                _uniqueBetId++;
                // The prefix and counter are joined with no separator, so a prefix of 12 and a
                // counter of 3 give "123". The ref is copied onto the instruction and comes back
                // on each instruction report.
                placeBetList[i].CustomerOrderRef = _currentProcessId + "" + _uniqueBetId;
                PlaceInstruction instruction = new PlaceInstruction();
                instruction.SelectionId = placeBetList[i].SelectionId;
                instruction.Handicap = 0;
                instruction.Side = placeBetList[i].Side;
                // The requested price and size are kept on the instruction so the later cancel and
                // replace can work out the reduction and restore the price.
                instruction.OriginalRequestPrice = placeBetList[i].Price;
                instruction.OriginalRequestSize = placeBetList[i].Size;
                instruction.OrderType = placeBetList[i].OrderType;
                instruction.CustomerOrderRef = placeBetList[i].CustomerOrderRef;
                if (instruction.OrderType == OrderType.LIMIT_ON_CLOSE)
                {
                    instruction.LimitOnCloseOrder = new LimitOnCloseOrder();
                    instruction.LimitOnCloseOrder.Price = Math.Round(placeBetList[i].Price, 2);
                    instruction.LimitOnCloseOrder.Liability = Math.Round(-placeBetList[i].Liability_LIMIT_ON_CLOSE, 2);
                }
                else if (instruction.OrderType == OrderType.LIMIT)
                {
                    instruction.LimitOrder = new LimitOrder();
                    instruction.LimitOrder.Price = Math.Round(placeBetList[i].Price, 2);
                    instruction.LimitOrder.Size = Math.Round(placeBetList[i].Size, 2);
                    instruction.LimitOrder.PersistenceType = placeBetList[i].PersistenceType;
                    // With MinBetSize 2 and a stake of 0.5, the order goes out at size 2 at an
                    // extreme price. It is later cut by 1.5, leaving 0.5, and repriced.
                    if (instruction.LimitOrder.Size < MinBetSize)
                    {
                        placeMinBet = true;
                        placeBetList[i].BelowMin = true;
                        belowMinBetIndex.Add(instruction.CustomerOrderRef);
                        instruction.LimitOrder.Size = Math.Round(MinBetSize, 2);
                        if (instruction.Side == Side.BACK)
                        {
                            instruction.LimitOrder.Price = 1000;
                        }
                        else
                        {
                            // A lay defaults to 1.01 unless _betfairBetAllowedDictionary holds an
                            // entry for the requested price and size with BelowMinLAYPrice set. In
                            // that case the entry's price, rounded to two places, is used.
                            instruction.LimitOrder.Price = 1.01;
                            var key = GetBetAllowedDictionaryKey(placeBetList[i].Price, placeBetList[i].Size);
                            BetAllowedInfo betAllowedInfo = null;
                            if (_betfairBetAllowedDictionary.TryGetValue(key, out betAllowedInfo))
                            {
                                if (betAllowedInfo.BelowMinLAYPrice != null)
                                {
                                    instruction.LimitOrder.Price = Math.Round(Convert.ToDouble(betAllowedInfo.BelowMinLAYPrice.Value), 2);
                                }
                            }
                        }
                    }
                }
                // Every instruction goes in this dictionary keyed by its ref, not only
                // below-minimum ones. Add throws if a ref repeats.
                betBelowMinDict.Add(instruction.CustomerOrderRef, instruction);
                instructions.Add(instruction);
            }

            // On a null report nothing has been placed, so betsPlaced is empty and the rollback
            // below sends an empty cancel list.
            var pReport = PlaceBets(marketId, instructions);
            ReplaceExecutionReport rReport = null;
            if (pReport == null)
            {
                cancelBets = true;
                NLog.Log(LogLevel.Error, "Error: PlaceExecutionReport pReport == null", "Logs");
                foreach (var bet in placeBetList)
                {
                    NLog.Log(LogLevel.Info, "Failed Bet: Side: " + bet.Side + " Price: " + bet.Price + " Size: " + bet.Size, "Logs");
                }
            }
            else if (pReport.Status != ExecutionReportStatus.SUCCESS)
            {
                // On a non-success report no ids are collected, so the rollback cancels nothing.
                // The log and event read the first instruction report's error code.
                cancelBets = true;
                foreach (var bet in placeBetList)
                {
                    NLog.Log(LogLevel.Info, "Failed PlaceBets Bet: Side: " + bet.Side + " Price: " + bet.Price + " Size: " + bet.Size, "Logs");
                }
                NLog.Log(LogLevel.Error, pReport.Status.ToString() + " " + pReport.ErrorCode.ToString() + " " + pReport.InstructionReports[0].ErrorCode.ToString(), "Logs");

                MarketEvents mEvent = new MarketEvents()
                {
                    EventTimeStamp = DateTime.Now,
                    EventName = "BET ERROR",
                    EventType = "BET ERROR",
                    MarketId = pReport.MarketId,
                    SystemName = "",
                    SystemDisplayName = "",
                    EventDetails = pReport.Status.ToString() + " " + pReport.ErrorCode.ToString() + " " + pReport.InstructionReports[0].ErrorCode.ToString(),
                    UniqueId = DateTime.UtcNow.ToString(),
                };
                MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);
            }
            else if (pReport.Status == ExecutionReportStatus.SUCCESS)
            {
                // betIdForInstruction maps ref to bet id and betPlacedDateDict maps bet id to
                // placed date. betsPlaced is the set of ids the rollback would cancel.
                foreach (var instructonRep in pReport.InstructionReports)
                {
                    betIdForInstruction.Add(instructonRep.Instruction.CustomerOrderRef, instructonRep.BetId);
                    betPlacedDateDict.Add(instructonRep.BetId, instructonRep.PlacedDate.Value);
                    betsPlaced.Add(instructonRep.BetId, instructonRep.BetId);
                }

                if (placeMinBet)
                {
                    // Each padded bet's report is found by its ref, and First throws if there is
                    // none. The bet is cut by MinBetSize minus its requested stake.
                    IList<CancelInstruction> cancelInstructions = new List<CancelInstruction>();
                    foreach (var customerOrderRef in belowMinBetIndex)
                    {
                        var betIdInstructionReport = pReport.InstructionReports.Where(x => x.Instruction.CustomerOrderRef == customerOrderRef).First();
                        CancelInstruction cancelInstruction = new CancelInstruction();
                        cancelInstruction.BetId = betIdInstructionReport.BetId;
                        cancelInstruction.SizeReduction = Math.Round(MinBetSize - betBelowMinDict[customerOrderRef].OriginalRequestSize, 2);
                        cancelInstructions.Add(cancelInstruction);
                    }
                    var cancelReport = CancelBets(marketId, cancelInstructions);
                    // Repricing happens only after the whole cancel call succeeds, and each bet
                    // goes back to its original requested price.
                    if (cancelReport.Status == CancelExecutionReportStatus.SUCCESS)
                    {
                        IList<ReplaceInstruction> replaceInstructions = new List<ReplaceInstruction>();
                        foreach (var customerOrderRef in belowMinBetIndex)
                        {
                            var betIdInstructionReport = pReport.InstructionReports.Where(x => x.Instruction.CustomerOrderRef == customerOrderRef).First();
                            ReplaceInstruction replaceInstruction = new ReplaceInstruction();
                            replaceInstruction.BetId = betIdInstructionReport.BetId;
                            replaceInstruction.NewPrice = Math.Round(betBelowMinDict[customerOrderRef].OriginalRequestPrice, 2);
                            replaceInstructions.Add(replaceInstruction);
                        }

                        rReport = ReplaceBets(marketId, replaceInstructions);
                        if (rReport.Status == ReplaceExecutionReportStatus.SUCCESS)
                        {
                            // A successful replacement creates a bet with a new id. A reverse
                            // lookup finds the ref that holds the cancelled bet's id and points it
                            // at the new id. The new placed date is stored, and the ids are
                            // swapped in betsPlaced so a rollback targets the live bet.
                            // Instructions whose placement did not succeed keep the original id.
                            foreach (var report in rReport.InstructionReports)
                            {
                                if (report.PlaceInstructionReport.Status == InstructionReportStatus.SUCCESS)
                                {
                                    var cancelBetId = report.CancelInstructionReport.Instruction.BetId;

                                    var betD = report.PlaceInstructionReport.BetId;
                                    var customerOrderRefKey = betIdForInstruction.FirstOrDefault(x => x.Value == cancelBetId).Key;
                                    betIdForInstruction[customerOrderRefKey] = betD;
                                    betPlacedDateDict.Add(betD, report.PlaceInstructionReport.PlacedDate.Value);
                                    betsPlaced.Remove(cancelBetId);
                                    betsPlaced.Add(betD, betD);
                                }
                            }
                        }
                        else
                        {
                            // A failed replace call logs every bet and marks the whole call for
                            // rollback.
                            cancelBets = true;
                            foreach (var bet in placeBetList)
                            {
                                NLog.Log(LogLevel.Info, "Failed BelowMin ReplaceBets Bet: Side: " + bet.Side + " Price: " + bet.Price + " Size: " + bet.Size, "Logs");
                            }
                            NLog.Log(LogLevel.Error, rReport.Status.ToString() + " " + rReport.ErrorCode.ToString() + " " + rReport.InstructionReports[0].ErrorCode.ToString(), "Logs");
                        }
                        // A bet whose cancel removed at least the requested reduction is recorded
                        // in belowMinCancelledBets under its originally placed id.
                        if (cancelReport.InstructionReports != null && cancelReport.InstructionReports.Count > 0)
                        {
                            foreach (var ins in cancelReport.InstructionReports)
                            {
                                var betId = ins.Instruction.BetId;
                                var requestedAmount = ins.Instruction.SizeReduction.Value;
                                if (ins.SizeCancelled >= requestedAmount)
                                {
                                    belowMinCancelledBets.AddOrUpdate(betId, betId, (key, oldValue) => betId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed cancel call logs every bet and marks the whole call for
                        // rollback.
                        cancelBets = true;
                        foreach (var bet in placeBetList)
                        {
                            NLog.Log(LogLevel.Info, "Failed BelowMin CancelBets Bet: Side: " + bet.Side + " Price: " + bet.Price + " Size: " + bet.Size, "Logs");
                        }
                        NLog.Log(LogLevel.Error, cancelReport.Status.ToString() + " " + cancelReport.ErrorCode.ToString() + " " + cancelReport.InstructionReports[0].ErrorCode.ToString(), "Logs");
                    }
                }
            }

            if (cancelBets)
            {
                // Rollback sends one cancel per id in betsPlaced with a null SizeReduction, which
                // the Betfair API treats as cancelling the whole remaining stake. The method
                // returns before recording, so a failed call adds nothing to BetsNotSettledDict
                // and skips the staking plan.
                var betIdsToCancel = betsPlaced.Keys;
                IList<CancelInstruction> exceptionCancelInstructions = new List<CancelInstruction>();
                foreach (var id in betIdsToCancel)
                {
                    CancelInstruction exceptionCancelInstructionee = new CancelInstruction();
                    exceptionCancelInstructionee.BetId = id;
                    exceptionCancelInstructionee.SizeReduction = null;
                    exceptionCancelInstructions.Add(exceptionCancelInstructionee);
                    NLog.Log(LogLevel.Info, "BetProcessFailed rollback bets by cancelling part failed bets, BetId: " + exceptionCancelInstructionee.BetId, "Logs");
                }

                CancelBets(marketId, exceptionCancelInstructions);
                return;
            }

            // Bets whose ref maps to a non-empty id are recorded. TimePlaced comes from the report
            // date, which for a padded bet is the replacement's date.
            for (int i = 0; i < placeBetList.Count; i++)
            {
                if (betIdForInstruction.TryGetValue(placeBetList[i].CustomerOrderRef, out var betId))
                {
                    if (!string.IsNullOrEmpty(betId))
                    {
                        placeBetList[i].BetId = betId;
                        placeBetList[i].TimePlaced = betPlacedDateDict[betId];
                        BetsNotSettledDict.AddOrUpdate(placeBetList[i].BetId, placeBetList[i], (key, oldValue) => placeBetList[i]);
                        BetIdToSystem.AddOrUpdate(placeBetList[i].BetId, placeBetList[i].SystemName, (key, oldValue) => placeBetList[i].SystemName);
                    }
                }
            }

            // The first settings entry whose SystemName equals the first bet's system is fetched
            // again by name, and its staking plan gets the whole list.
            var betControlSettings = SystemSettingsDict.ToArray().Select(x => x.Value).ToList();
            foreach (ControlSettings cs in betControlSettings)
            {
                if (cs.SystemName == placeBetList.First().SystemName)
                {
                    if (SystemSettingsDict.TryGetValue(cs.SystemName, out var ce))
                    {
                        ce.StakingPlan.CalcBet(placeBetList);
                    }
                    break;
                }
            }
        }
    }
}
