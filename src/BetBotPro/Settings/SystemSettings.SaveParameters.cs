/*
 * Builds the named SQLite parameters that carry one betting system's saved settings into a
 * database command. The single method reads a ControlSettings object, plus the instance name held
 * on this SystemSettings object, and wraps each value in a parameter named after its placeholder.
 * The command text these parameters are attached to must use the same "@" names. The settings fall
 * into groups: the system's identity and active flag, checklists saved as text, bet timing, odds
 * and money limits, stop conditions, staking-plan options, selection sequences, extra scenario
 * filters, and the simulated and live cycle counters.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BetBotPro.Helpers;
using BetBotPro.ViewModels;
using GBE_Data;

namespace BetBotPro.Settings
{
    public partial class SystemSettings : NotifyPropertyBase
    {
        private List<SQLiteParameter> ExistingSystemParameters(ControlSettings cs)
        {
            // Values are passed as they stand, with no range checks or conversions, except
            // FirstTrapWin. FirstTrapWin is coalesced so that a null becomes 0 while any set value
            // passes through unchanged: null gives 0, and 3 gives 3. Placeholder names must appear
            // in the command text exactly as spelled here, including "@oSOrderCheckedItems" with
            // its lowercase first letter. The CycleSimLive_Sim_ and CycleSimLive_Liv_ groups hold
            // the same ten counters in parallel, for the simulated and the live side. Both sets
            // are saved together on each call, so a save stores the state of the two sides at the
            // same moment.
            return new List<SQLiteParameter>
            {
                new SQLiteParameter("@Instance", instanceName),
                new SQLiteParameter("@SystemIndex", cs.SystemIndex),
                new SQLiteParameter("@SystemNotes", cs.SystemNotes),
                new SQLiteParameter("@SystemActive", cs.SystemActive),

                new SQLiteParameter("@CountryCheckedItems", cs.CountryCheckedItemsText),
                new SQLiteParameter("@EventTypeCheckedItems", cs.EventTypeCheckedItemsText),
                new SQLiteParameter("@MarketTypeCheckedItems", cs.MarketTypeCheckedItemsText),

                new SQLiteParameter("@BetType", cs.BetType),
                new SQLiteParameter("@BetTimeOption", cs.BetTimeOption),
                new SQLiteParameter("@BetTimeStart", cs.BetTimeStart),
                new SQLiteParameter("@BetTimeEnd", cs.BetTimeEnd),

                new SQLiteParameter("@MinOdds", cs.MinOdds),
                new SQLiteParameter("@MaxOdds", cs.MaxOdds),
                new SQLiteParameter("@MinPercentMoney", cs.MinPercentMoney),
                new SQLiteParameter("@MaxPercentMoney", cs.MaxPercentMoney),
                new SQLiteParameter("@FixedPriceBetEnabled", cs.FixedPriceBetEnabled),
                new SQLiteParameter("@FixedPriceBet", cs.FixedPriceBet),
                new SQLiteParameter("@MinRunners", cs.MinRunners),
                new SQLiteParameter("@MaxRunners", cs.MaxRunners),
                new SQLiteParameter("@MaxBackLayPriceRatio", cs.MaxBackLayPriceRatio),
                new SQLiteParameter("@MaxStakeLiability", cs.MaxStakeLiability),
                new SQLiteParameter("@MinNumberofBets", cs.MinNumberofBets),
                new SQLiteParameter("@MaxNumberOfBets", cs.MaxNumberOfBets),
                new SQLiteParameter("@MinAmountMatched", cs.MinAmountMatched),

                new SQLiteParameter("@MaxBackBook", cs.MaxBackBook),
                new SQLiteParameter("@MinLayBook", cs.MinLayBook),

                new SQLiteParameter("@MinPlaceWinners", cs.MinPlaceWinners),
                new SQLiteParameter("@MaxPlaceWinners", cs.MaxPlaceWinners),

                new SQLiteParameter("@LossAmount", cs.LossAmount),
                new SQLiteParameter("@ProfitAmount", cs.ProfitAmount),

                new SQLiteParameter("@MaxLosers", cs.MaxLosers),
                new SQLiteParameter("@MaxWinners", cs.MaxWinners),
                new SQLiteParameter("@ConsecutiveLosers", cs.ConsecutiveLosers),
                new SQLiteParameter("@ConsecutiveWinners", cs.ConsecutiveWinners),

                new SQLiteParameter("@TrailingStop", cs.TrailingStop),
                new SQLiteParameter("@BankIncrease", cs.BankIncrease),
                new SQLiteParameter("@BankPercIncrease", cs.BankPercIncrease),

                new SQLiteParameter("@BetonBSP", cs.BetonBSP),
                new SQLiteParameter("@UnsettledBetsAllowed", cs.UnsettledBetsAllowed),
                new SQLiteParameter("@UnsettledBetsAnySystem", cs.UnsettledBetsAnySystem),
                new SQLiteParameter("@TickOffset", cs.TickOffset),
                new SQLiteParameter("@SkipReserves", cs.SkipReserves),
                new SQLiteParameter("@PriceBasis", cs.PriceBasis),
                new SQLiteParameter("@KeepInplay", cs.KeepInplay),
                new SQLiteParameter("@IncludeCommission", cs.IncludeCommission),

                new SQLiteParameter("@UseResultsProfitLoss", cs.UseResultsProfitLoss),
                new SQLiteParameter("@VirtualWalletAmount", cs.VirtualWalletAmount),

                new SQLiteParameter("@StakingPlanSelected", cs.StakingPlanSelected),
                new SQLiteParameter("@PersistStaking", cs.PersistStaking),
                new SQLiteParameter("@OutputBetCalcs", cs.OutputBetCalcs),

                new SQLiteParameter("@FixedStake", cs.FixedStake),
                new SQLiteParameter("@PercBankStake_PercBank", cs.PercBankStake_PercBank),
                new SQLiteParameter("@PercBankStake_AdjustUpwardOnly", cs.PercBankStake_AdjustUpwardOnly),

                new SQLiteParameter("@RecoveryStake_InitialStake", cs.RecoveryStake_InitialStake),
                new SQLiteParameter("@RecoveryStake_Recovery", cs.RecoveryStake_Recovery),
                new SQLiteParameter("@RecoveryStake_Action", cs.RecoveryStake_Action),
                new SQLiteParameter("@RecoveryStake_Cycles", cs.RecoveryStake_Cycles),

                new SQLiteParameter("@RecoveryStake2_InitialStake", cs.RecoveryStake2_InitialStake),
                new SQLiteParameter("@RecoveryStake2_Recovery", cs.RecoveryStake2_Recovery),
                new SQLiteParameter("@RecoveryStake2_Action", cs.RecoveryStake2_Action),
                new SQLiteParameter("@RecoveryStake2_Cycles", cs.RecoveryStake2_Cycles),
                new SQLiteParameter("@RecoveryStake2_BetsPerCycle", cs.RecoveryStake2_BetsPerCycle),

                new SQLiteParameter("@FixedLiabilityStake_Stake", cs.FixedLiabilityStake_Stake),
                new SQLiteParameter("@FixedLiabilityStake_Recovery", cs.FixedLiabilityStake_Recovery),
                new SQLiteParameter("@FixedLiabilityStake_Action", cs.FixedLiabilityStake_Action),
                new SQLiteParameter("@FixedLiabilityStake_Cycles", cs.FixedLiabilityStake_Cycles),

                new SQLiteParameter("@TargetLiabilityStake_Stake", cs.FixedLiabilityStake_Stake), // SAME AS FIXED LIAB!!
                new SQLiteParameter("@PercBankLiabilityStake_PercStake", cs.PercBankLiabilityStake_PercStake),

                new SQLiteParameter("@LossPotRecoveryStake_InitialStake", cs.LossPotRecoveryStake_InitialStake),
                new SQLiteParameter("@LossPotRecoveryStake_Recovery", cs.LossPotRecoveryStake_Recovery),
                new SQLiteParameter("@LossPotRecoveryStake_Cycles", cs.LossPotRecoveryStake_Cycles),
                new SQLiteParameter("@LossPotRecoveryStake_Action", cs.LossPotRecoveryStake_Action),
                new SQLiteParameter("@LossPotRecoveryStake_MaxLiability", cs.LossPotRecoveryStake_MaxLiability),

                new SQLiteParameter("@FibonacciSequenceStake_InitialStake", cs.FibonacciSequenceStake_InitialStake),
                new SQLiteParameter("@FibonacciSequenceStake_Cycles", cs.FibonacciSequenceStake_Cycles),
                new SQLiteParameter("@FibonacciSequenceStake_Action", cs.FibonacciSequenceStake_Action),
                new SQLiteParameter("@FibonacciSequenceStake_RevertAfterWin", cs.FibonacciSequenceStake_RevertAfterWin),

                new SQLiteParameter("@RensatixStakingPlan_Band1LowOdds", cs.RensatixStakingPlan_Band1LowOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band1HighOdds", cs.RensatixStakingPlan_Band1HighOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band1PercBank", cs.RensatixStakingPlan_Band1PercBank),
                new SQLiteParameter("@RensatixStakingPlan_Band2LowOdds", cs.RensatixStakingPlan_Band2LowOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band2HighOdds", cs.RensatixStakingPlan_Band2HighOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band2PercBank", cs.RensatixStakingPlan_Band2PercBank),
                new SQLiteParameter("@RensatixStakingPlan_Band3LowOdds", cs.RensatixStakingPlan_Band3LowOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band3HighOdds", cs.RensatixStakingPlan_Band3HighOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band3PercBank", cs.RensatixStakingPlan_Band3PercBank),
                new SQLiteParameter("@RensatixStakingPlan_Band4LowOdds", cs.RensatixStakingPlan_Band4LowOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band4HighOdds", cs.RensatixStakingPlan_Band4HighOdds),
                new SQLiteParameter("@RensatixStakingPlan_Band4PercBank", cs.RensatixStakingPlan_Band4PercBank),

                new SQLiteParameter("@Lay1to4StakingPlan_Stake", cs.Lay1to4StakingPlan_Stake),

                new SQLiteParameter("@Lay88StakingPlan_Stake", cs.Lay88StakingPlan_Stake),
                new SQLiteParameter("@Lay88StakingPlan_StakePerc", cs.Lay88StakingPlan_StakePerc),

                new SQLiteParameter("@TargetProfitStakingPlan_InitialStake", cs.TargetProfitStakingPlan_InitialStake),
                new SQLiteParameter("@TargetProfitStakingPlan_Recovery", cs.TargetProfitStakingPlan_Recovery),
                new SQLiteParameter("@TargetProfitStakingPlan_Cycles", cs.TargetProfitStakingPlan_Cycles),
                new SQLiteParameter("@TargetProfitStakingPlan_Action", cs.TargetProfitStakingPlan_Action),
                new SQLiteParameter("@TargetProfitStakingPlan_BetsPerCycle", cs.TargetProfitStakingPlan_BetsPerCycle),

                new SQLiteParameter("@DAlembertStakingPlan_InitialStake", cs.DAlembertStakingPlan_InitialStake),
                new SQLiteParameter("@DAlembertStakingPlan_ResetLimit", cs.DAlembertStakingPlan_ResetLimit),

                new SQLiteParameter("@ProfitPerRaceStakingPlan_InitialStake", cs.ProfitPerRaceStakingPlan_InitialStake),

                new SQLiteParameter("@RetirementStakingPlan_PercStake", cs.RetirementStakingPlan_PercStake),
                new SQLiteParameter("@RetirementStakingPlan_AvgOdds", cs.RetirementStakingPlan_AvgOdds),
                new SQLiteParameter("@RetirementStakingPlan_AdjustUpwardsOnly", cs.RetirementStakingPlan_AdjustUpwardsOnly),

                new SQLiteParameter("@AccumulatorStake_InitialStake", cs.AccumulatorStake_InitialStake),
                new SQLiteParameter("@AccumulatorStake_WinnerBets", cs.AccumulatorStake_WinnerBets),
                new SQLiteParameter("@AccumulatorStake_MinimumOdds", cs.AccumulatorStake_MinimumOdds),
                new SQLiteParameter("@AccumulatorStake_AdjustLastWinnerBet", cs.AccumulatorStake_AdjustLastWinnerBet),
                new SQLiteParameter("@AccumulatorStake_ProfitOnly", cs.AccumulatorStake_ProfitOnly),

                new SQLiteParameter("@CustomMultiplier_InitialStake", cs.CustomMultiplier_InitialStake),
                new SQLiteParameter("@CustomMultiplierSequence", cs.CustomMultiplierSequence),

                new SQLiteParameter("@SelectionOption", cs.SelectionOption),

                new SQLiteParameter("@FSFavsCheckedItems", cs.FSFavsCheckedItemsText),
                new SQLiteParameter("@FSExcFavsCheckedItems", cs.FSExcFavsCheckedItemsText),
                new SQLiteParameter("@oSOrderCheckedItems", cs.OSOrderCheckedItemsText),

                new SQLiteParameter("@TrapStallSequence", cs.TrapStallSequence),
                new SQLiteParameter("@FavouriteSequence", cs.FavouriteSequence),

                new SQLiteParameter("@MultipleTrapStallCheckedItems", cs.MultipleTrapStallCheckedItemsText),
                new SQLiteParameter("@WaitForTwoInRow", cs.WaitForTwoInRow),
                new SQLiteParameter("@FirstTrapWin", cs.FirstTrapWin ?? 0),

                new SQLiteParameter("@ExtraScenariosFilter", cs.ExtraScenariosFilter),
                new SQLiteParameter("@ExtraScenariosRecordsMin", cs.ExtraScenariosRecordsMin),
                new SQLiteParameter("@ExtraScenariosRecordsMax", cs.ExtraScenariosRecordsMax),
                new SQLiteParameter("@ExtraScenarios2Filter", cs.ExtraScenarios2Filter),
                new SQLiteParameter("@ExtraScenarios2Name", cs.ExtraScenarios2Name),

                new SQLiteParameter("@CycleSimLive_Active", cs.CycleSimLive_Active),
                new SQLiteParameter("@CycleSimLive_Cycles", cs.CycleSimLive_Cycles),
                new SQLiteParameter("@CycleSimLive_StartWith", cs.CycleSimLive_StartWith),
                new SQLiteParameter("@CycleSimLive_ResetStakingOnCycleChange", cs.CycleSimLive_ResetStakingOnCycleChange),

                new SQLiteParameter("@CycleSimLive_Sim_PL", cs.CycleSimLive_Sim_PL),
                new SQLiteParameter("@CycleSimLive_Sim_Balance1", cs.CycleSimLive_Sim_Balance1),
                new SQLiteParameter("@CycleSimLive_Sim_Balance2", cs.CycleSimLive_Sim_Balance2),
                new SQLiteParameter("@CycleSimLive_Sim_Wins", cs.CycleSimLive_Sim_Wins),
                new SQLiteParameter("@CycleSimLive_Sim_Losses", cs.CycleSimLive_Sim_Losses),
                new SQLiteParameter("@CycleSimLive_Sim_WinsConsec", cs.CycleSimLive_Sim_WinsConsec),
                new SQLiteParameter("@CycleSimLive_Sim_LossesConsec", cs.CycleSimLive_Sim_LossesConsec),
                new SQLiteParameter("@CycleSimLive_Sim_BetNo", cs.CycleSimLive_Sim_BetNo),
                new SQLiteParameter("@CycleSimLive_Sim_ToRecoverTotal", cs.CycleSimLive_Sim_ToRecoverTotal),
                new SQLiteParameter("@CycleSimLive_Sim_ToRecoverInCycle", cs.CycleSimLive_Sim_ToRecoverInCycle),

                new SQLiteParameter("@CycleSimLive_Liv_PL", cs.CycleSimLive_Liv_PL),
                new SQLiteParameter("@CycleSimLive_Liv_Balance1", cs.CycleSimLive_Liv_Balance1),
                new SQLiteParameter("@CycleSimLive_Liv_Balance2", cs.CycleSimLive_Liv_Balance2),
                new SQLiteParameter("@CycleSimLive_Liv_Wins", cs.CycleSimLive_Liv_Wins),
                new SQLiteParameter("@CycleSimLive_Liv_Losses", cs.CycleSimLive_Liv_Losses),
                new SQLiteParameter("@CycleSimLive_Liv_WinsConsec", cs.CycleSimLive_Liv_WinsConsec),
                new SQLiteParameter("@CycleSimLive_Liv_LossesConsec", cs.CycleSimLive_Liv_LossesConsec),
                new SQLiteParameter("@CycleSimLive_Liv_BetNo", cs.CycleSimLive_Liv_BetNo),
                new SQLiteParameter("@CycleSimLive_Liv_ToRecoverTotal", cs.CycleSimLive_Liv_ToRecoverTotal),
                new SQLiteParameter("@CycleSimLive_Liv_ToRecoverInCycle", cs.CycleSimLive_Liv_ToRecoverInCycle),

                new SQLiteParameter("@ConsecutiveWins_InitialStake", cs.ConsecutiveWins_InitialStake),
                new SQLiteParameter("@ConsecutiveWinsSequence", cs.ConsecutiveWinsSequence),
                new SQLiteParameter("@ConsecutiveWins_CycleTarget", cs.ConsecutiveWins_CycleTarget),
                new SQLiteParameter("@ConsecutiveWins_StayAtMax", cs.ConsecutiveWins_StayAtMax),

                new SQLiteParameter("@MaxBookOfSelections", cs.MaxBookOfSelections),

                new SQLiteParameter("@LayPercentUpDown_StartingBalance", cs.LayPercentUpDown_StartingBalance),
                new SQLiteParameter("@LayPercentUpDown_StakePercent", cs.LayPercentUpDown_StakePercent),
                new SQLiteParameter("@LayPercentUpDown_IfBetWins", cs.LayPercentUpDown_IfBetWins),
                new SQLiteParameter("@LayPercentUpDown_IfBetLoses", cs.LayPercentUpDown_IfBetLoses),

                new SQLiteParameter("@OnePoint_StakePercentage", cs.OnePoint_StakePercentage),
                new SQLiteParameter("@OnePoint_UseFixedPercentage", cs.OnePoint_UseFixedPercentage),

                new SQLiteParameter("@ProConservative_Target", cs.ProConservative_Target),
                new SQLiteParameter("@ProConservative_Divisor", cs.ProConservative_Divisor),
                new SQLiteParameter("@ProConservative_TLMultiplier", cs.ProConservative_TLMultiplier),
                new SQLiteParameter("@ProConservative_TLDivideBy4", cs.ProConservative_TLDivideBy4),
                new SQLiteParameter("@ProConservative_MaxSeriesProfit", cs.ProConservative_MaxSeriesProfit),
                new SQLiteParameter("@ProConservative_MinStake", cs.ProConservative_MinStake),
                new SQLiteParameter("@ProConservative_MaxStake", cs.ProConservative_MaxStake)

            };
        }
    }
}
